CREATE DATABASE IF NOT EXISTS db_lantevia;
USE db_lantevia;

CREATE TABLE users (
    idusers INT AUTO_INCREMENT PRIMARY KEY,
    username VARCHAR(45) NOT NULL,
    password VARCHAR(60) NOT NULL,
    wallet DECIMAL(10,2) NOT NULL DEFAULT 0
);

CREATE TABLE products (
    idproducts INT AUTO_INCREMENT PRIMARY KEY,
    productName VARCHAR(45),
    productType INT NOT NULL,
    productPrice DECIMAL(10,2) NOT NULL,
    productDescription TEXT,
    imagePath VARCHAR(255),
    downloadPath VARCHAR(255)
);

CREATE TABLE cart (
    idusers INT NOT NULL,
    idproducts INT NOT NULL
);

CREATE TABLE orders (
    idusers INT NOT NULL,
    idproducts INT NOT NULL
);

INSERT INTO products (productName, productType, productPrice, productDescription) VALUES
    ('Avaruusseikkailu', 1, 19.90, 'Toimintapeli avaruudessa.'),
    ('Metsäretki', 1, 9.50, 'Rauhallinen tutkimuspeli.'),
    ('Ralli 2', 1, 24.00, 'Autopeli kymmenellä radalla.'),
    ('Shakkimestari', 1, 4.99, 'Shakkia tietokonetta vastaan.'),
    ('Tekstieditori', 2, 12.00, 'Kevyt editori ohjelmoijille.'),
    ('Kuvankäsittely', 2, 29.90, 'Kuvien rajaus ja värien säätö.'),
    ('Varmuuskopio', 2, 15.00, 'Tiedostojen ajastettu varmuuskopiointi.'),
    ('Pikselifontit', 3, 3.50, 'Fonttipaketti peleihin.'),
    ('Äänitehosteet', 3, 7.90, 'Sata äänitehostetta.'),
    ('Taustakuvat', 3, 2.00, 'Kaksikymmentä taustakuvaa.');
